CREATE TABLE IF NOT EXISTS contacts (
    id serial PRIMARY KEY,
    full_name text NOT NULL,
    email text
);
